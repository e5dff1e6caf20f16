// Stand-in for QuavaRio's GraphQL API and realtime socket.io server, which are the maker's own service.
// Only what BranoTix asks of them: the three queries it sends (streamManagerByKey, meetingStatusById,
// validateLocal) and the socket.io events it emits and listens for. Started with `node server.js`; it
// answers at App.config's production addresses: GraphQL at http://localhost:4000/graphql, socket.io at
// http://localhost:3000.
const crypto = require('crypto');
const http = require('http');
const { buildSchema, graphql } = require('graphql');
const socketIo = require('socket.io');
const meetings = require('./meetings.json');

const GRAPHQL_PORT = 4000;
const REALTIME_PORT = 3000;

// The events the program streams; each is printed on one line with its arguments.
const STREAM_EVENTS = ['data', 'cvdata', 'bridgeDbOperations', 'caseviewDbOperations', 'insertLine',
    'deleteBetweenLine', 'clearSteno', 'saveCurrentSession'];

// socket id -> { room, user } of every streamer joined with joinRealtimeUser
const joinedUsers = new Map();

const schema = buildSchema(`
    type MeetData {
        name: String
        meetName: String
        email: String
        guestEmail: String
        micStatus: Boolean
        camStatus: Boolean
        Acc_ID: String
        hostId: String
        host: String
        createdAt: String
        scheduledAt: String
        endDateTime: String
        repeatCycle: String
        enableJoin: Boolean
        enableTwilio: Boolean
        requireVerification: Boolean
        isHost: Boolean
        enableWebinar: Boolean
        accountType: String
        enableWaitingRoom: Boolean
        enableMediaServer: Boolean
        group: String
        userId: String
        guestPermissions: String
        expired: Boolean
    }

    type StreamManager {
        meetId: String
        domain: String
        key: String
        type: String
        meetData: MeetData
    }

    type UserInfo {
        name: String
        isHost: Boolean
        isMuted: Boolean
        isCamEnabled: Boolean
        group: String
        isRealTimeUser: Boolean
        displayName: String
    }

    type MeetingStatus {
        userInfo: [UserInfo]
    }

    type Validation {
        inactive: Boolean
        date: String
    }

    type Query {
        streamManagerByKey(key: String!): StreamManager!
        meetingStatusById(meetId: String!, isHost: Boolean, breakoutMeetId: String): MeetingStatus!
        validateLocal(loginId: String): Validation!
    }
`);

// The fields are non-null, so an error in one leaves the answer with no data at all.
const root = {
    streamManagerByKey: ({ key }) => {
        const meeting = meetings.find(m => m.key === key);
        if (!meeting) throw new Error('Invalid key');
        return meeting;
    },
    meetingStatusById: ({ meetId }) => ({
        userInfo: [...joinedUsers.values()].filter(joined => joined.room === meetId).map(joined => joined.user)
    }),
    validateLocal: () => {
        throw new Error('Activation key refused');
    }
};

const graphqlServer = http.createServer((request, response) => {
    if (request.method !== 'POST' || request.url.split('?')[0] !== '/graphql') {
        response.writeHead(404);
        response.end();
        return;
    }

    let body = '';
    request.on('data', chunk => body += chunk);
    request.on('end', async () => {
        let result;
        try {
            const { query, variables } = JSON.parse(body);
            result = await graphql({ schema, source: query, rootValue: root, variableValues: variables });
        } catch (error) {
            result = { errors: [{ message: error.message }] };
        }
        response.writeHead(200, { 'Content-Type': 'application/json' });
        response.end(JSON.stringify(result));
    });
});

const io = socketIo(REALTIME_PORT);

io.on('connection', socket => {
    console.log(`connected ${socket.id}`);

    socket.on('joinRealtimeUser', peer => {
        const peerData = typeof peer === 'string' ? JSON.parse(peer) : peer;
        const sessionId = crypto.randomUUID();
        socket.join(peerData.roomid);
        joinedUsers.set(socket.id, {
            room: peerData.roomid,
            user: {
                name: peerData.name,
                isHost: !!peerData.isHost,
                isMuted: !peerData.micStatus,
                isCamEnabled: !!peerData.camStatus,
                group: peerData.group,
                isRealTimeUser: true,
                displayName: 'CSR'
            }
        });
        console.log(`joinRealtimeUser ${peerData.name} in ${peerData.roomid}, session ${sessionId}`);
        socket.emit('sessionAssigned', sessionId);
    });

    STREAM_EVENTS.forEach(event => socket.on(event, (...args) => {
        console.log(`${event} ${args.map(arg => typeof arg === 'string' ? arg : JSON.stringify(arg)).join(' | ')}`);
    }));

    socket.on('disconnect', () => {
        const joined = joinedUsers.get(socket.id);
        console.log(`disconnected ${socket.id}`);
        if (!joined) return;
        joinedUsers.delete(socket.id);
        socket.to(joined.room).emit('userLeft', joined.user.name);
    });
});

graphqlServer.listen(GRAPHQL_PORT, () => {
    console.log(`GraphQL at http://localhost:${GRAPHQL_PORT}/graphql, socket.io at http://localhost:${REALTIME_PORT}`);
});
